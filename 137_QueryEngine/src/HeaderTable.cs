/*
 * Stores header fields either as a fixed static list or as an append-only dynamic list, chosen by
 * the constructor flag. The static form loads 99 entries whose positions are the indices written
 * on the wire, so their order must not change. The dynamic form starts empty. AddEntry appends,
 * adds name length plus value length plus 32 to ByteSize and bumps the insert count. Only
 * LoadStaticTable clears the list, so a dynamic entry's position equals the insert count when it
 * was added. Capacity is only stored; AddEntry never checks it, leaving that to callers such as
 * FieldSectionCodec.InsertDecoderEntry.
 */
using System;

namespace QueryEngine
{
    internal sealed class HeaderTable
    {
        /// <summary>
        /// True for dynamic tables; it only decides whether the constructor loads the static
        /// entries.
        /// </summary>
        private bool _isDynamic;
        private ExtensionList _entries = new ExtensionList();
        public long BaseIndex = 0L;
        private long _insertCount = 0L;
        private long _capacity = 0L;
        /// <summary>
        /// Running cost of all added entries. It is public so callers can compare it with
        /// GetCapacity themselves.
        /// </summary>
        public long ByteSize = 0L;
        /// <summary>
        /// Read by FieldSectionCodec as the insert total when decoding a Required Insert Count;
        /// this class does not change it.
        /// </summary>
        public long KnownReceivedCount = 0L;

        public HeaderTable(bool elb)
        {
            _isDynamic = elb;
            if (!_isDynamic)
            {
                this.LoadStaticTable();
            }
        }

        public long GetCapacity()
        {
            long bret = this._capacity;
            return bret;
        }

        /// <summary>
        /// Stores the value only; existing entries are kept even if they now exceed it.
        /// </summary>
        public void SetCapacity(long elb)
        {
            this._capacity = elb;
        }

        public int GetCount()
        {
            int bret = this._entries.Count;
            return bret;
        }

        /// <summary>
        /// Counts AddEntry calls. For a static table it stays 0 even though GetCount reports 99.
        /// </summary>
        public long GetInsertCount()
        {
            long bret = this._insertCount;
            return bret;
        }

        /// <summary>
        /// Scans from position 0 and returns the first hit, so the lowest index wins. Names are
        /// compared through ByteStringHelper.CD and values with ordinal, case-sensitive string
        /// equality. In the static table, ":method" with "GET" sits at position 17.
        /// </summary>
        public int FindExactMatch(string elb, string elb2)
        {
            int bret = 0;
            while (bret < _entries.Count)
            {
                HeaderField elm = (HeaderField)(_entries[bret]);
                if (ByteStringHelper.CD(elm.GetName(), elb) && elm.GetValue().Equals(elb2))
                {
                    return bret;
                }
                bret++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the first entry whose name matches. The first ":status" entry, position 24 with
        /// "103", comes ahead of the block at 63 to 71.
        /// </summary>
        public int FindNameMatch(string elb)
        {
            int bret = 0;
            while (bret < _entries.Count)
            {
                HeaderField elm = (HeaderField)(_entries[bret]);
                if (ByteStringHelper.CD(elm.GetName(), elb))
                {
                    return bret;
                }
                bret++;
            }

            return -1;
        }

        /// <summary>
        /// The index is a list position; for a dynamic table that is the absolute insert index.
        /// </summary>
        public HeaderField GetEntry(int elb)
        {
            HeaderField bret = (HeaderField)_entries[elb];
            return bret;
        }

        public bool HasExactMatch(string elb, string elb2)
        {
            bool bret = false;
            return bret;
        }

        /// <summary>
        /// Returns the new entry's position. Example: on an empty table, AddEntry("x-id", "42")
        /// returns 0, sets ByteSize to 38 and sets the insert count to 1.
        /// </summary>
        public int AddEntry(string elb, string elb2)
        {
            _entries.Add(new HeaderField(elb, elb2));

            ByteSize += elb.Length + elb2.Length + 32;
            _insertCount++;

            int bret = _entries.Count - 1;
            return bret;
        }

        /// <summary>
        /// Fills positions 0 to 98 in exactly this order.
        /// </summary>
        private void LoadStaticTable()
        {
            _entries.Clear();
            _entries.Add(new HeaderField(":authority", ""));
            _entries.Add(new HeaderField(":path", "/"));
            _entries.Add(new HeaderField("age", "0"));
            _entries.Add(new HeaderField("content-disposition", ""));
            _entries.Add(new HeaderField("content-length", "0"));
            _entries.Add(new HeaderField("cookie", ""));
            _entries.Add(new HeaderField("date", ""));
            _entries.Add(new HeaderField("etag", ""));
            _entries.Add(new HeaderField("if-modified-since", ""));
            _entries.Add(new HeaderField("if-none-match", ""));
            _entries.Add(new HeaderField("last-modified", ""));
            _entries.Add(new HeaderField("link", ""));
            _entries.Add(new HeaderField("location", ""));
            _entries.Add(new HeaderField("referer", ""));
            _entries.Add(new HeaderField("set-cookie", ""));
            _entries.Add(new HeaderField(":method", "CONNECT"));
            _entries.Add(new HeaderField(":method", "DELETE"));
            _entries.Add(new HeaderField(":method", "GET"));
            _entries.Add(new HeaderField(":method", "HEAD"));
            _entries.Add(new HeaderField(":method", "OPTIONS"));
            _entries.Add(new HeaderField(":method", "POST"));
            _entries.Add(new HeaderField(":method", "PUT"));
            _entries.Add(new HeaderField(":scheme", "http"));
            _entries.Add(new HeaderField(":scheme", "https"));
            _entries.Add(new HeaderField(":status", "103"));
            _entries.Add(new HeaderField(":status", "200"));
            _entries.Add(new HeaderField(":status", "304"));
            _entries.Add(new HeaderField(":status", "404"));
            _entries.Add(new HeaderField(":status", "503"));
            _entries.Add(new HeaderField("accept", "*/*"));
            _entries.Add(new HeaderField("accept", "application/dns-message"));
            _entries.Add(new HeaderField("accept-encoding", "gzip, deflate, br"));
            _entries.Add(new HeaderField("accept-ranges", "bytes"));
            _entries.Add(new HeaderField("access-control-allow-headers", "cache-control"));
            _entries.Add(new HeaderField("access-control-allow-headers", "content-type"));
            _entries.Add(new HeaderField("access-control-allow-origin", "*"));
            _entries.Add(new HeaderField("cache-control", "max-age=0"));
            _entries.Add(new HeaderField("cache-control", "max-age=2592000"));
            _entries.Add(new HeaderField("cache-control", "max-age=604800"));
            _entries.Add(new HeaderField("cache-control", "no-cache"));
            _entries.Add(new HeaderField("cache-control", "no-store"));
            _entries.Add(new HeaderField("cache-control", "public, max-age=31536000"));
            _entries.Add(new HeaderField("content-encoding", "br"));
            _entries.Add(new HeaderField("content-encoding", "gzip"));
            _entries.Add(new HeaderField("content-type", "application/dns-message"));
            _entries.Add(new HeaderField("content-type", "application/javascript"));
            _entries.Add(new HeaderField("content-type", "application/json"));
            _entries.Add(new HeaderField("content-type", "application/x-www-form-urlencoded"));
            _entries.Add(new HeaderField("content-type", "image/gif"));
            _entries.Add(new HeaderField("content-type", "image/jpeg"));
            _entries.Add(new HeaderField("content-type", "image/png"));
            _entries.Add(new HeaderField("content-type", "text/css"));
            _entries.Add(new HeaderField("content-type", "text/html; charset=utf-8"));
            _entries.Add(new HeaderField("content-type", "text/plain"));
            _entries.Add(new HeaderField("content-type", "text/plain;charset=utf-8"));
            _entries.Add(new HeaderField("range", "bytes=0-"));
            _entries.Add(new HeaderField("strict-transport-security", "max-age=31536000"));
            _entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains"));
            _entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains;preload"));
            _entries.Add(new HeaderField("vary", "accept-encoding"));
            _entries.Add(new HeaderField("vary", "origin"));
            _entries.Add(new HeaderField("x-content-type-options", "nosniff"));
            _entries.Add(new HeaderField("x-xss-protection", "1; mode=block"));
            _entries.Add(new HeaderField(":status", "100"));
            _entries.Add(new HeaderField(":status", "204"));
            _entries.Add(new HeaderField(":status", "206"));
            _entries.Add(new HeaderField(":status", "302"));
            _entries.Add(new HeaderField(":status", "400"));
            _entries.Add(new HeaderField(":status", "403"));
            _entries.Add(new HeaderField(":status", "421"));
            _entries.Add(new HeaderField(":status", "425"));
            _entries.Add(new HeaderField(":status", "500"));
            _entries.Add(new HeaderField("accept-language", ""));
            _entries.Add(new HeaderField("access-control-allow-credentials", "FALSE"));
            _entries.Add(new HeaderField("access-control-allow-credentials", "TRUE"));
            _entries.Add(new HeaderField("access-control-allow-headers", "*"));
            _entries.Add(new HeaderField("access-control-allow-methods", "get"));
            _entries.Add(new HeaderField("access-control-allow-methods", "get, post, options"));
            _entries.Add(new HeaderField("access-control-allow-methods", "options"));
            _entries.Add(new HeaderField("access-control-expose-headers", "content-length"));
            _entries.Add(new HeaderField("access-control-request-headers", "content-type"));
            _entries.Add(new HeaderField("access-control-request-method", "get"));
            _entries.Add(new HeaderField("access-control-request-method", "post"));
            _entries.Add(new HeaderField("alt-svc", "clear"));
            _entries.Add(new HeaderField("authorization", ""));
            _entries.Add(new HeaderField("content-security-policy", "script-src 'none';object-src 'none';base-uri 'none'"));
            _entries.Add(new HeaderField("early-data", "1"));
            _entries.Add(new HeaderField("expect-ct", ""));
            _entries.Add(new HeaderField("forwarded", ""));
            _entries.Add(new HeaderField("if-range", ""));
            _entries.Add(new HeaderField("origin", ""));
            _entries.Add(new HeaderField("purpose", "prefetch"));
            _entries.Add(new HeaderField("server", ""));
            _entries.Add(new HeaderField("timing-allow-origin", "*"));
            _entries.Add(new HeaderField("upgrade-insecure-requests", "1"));
            _entries.Add(new HeaderField("user-agent", ""));
            _entries.Add(new HeaderField("x-forwarded-for", ""));
            _entries.Add(new HeaderField("x-frame-options", "deny"));
            _entries.Add(new HeaderField("x-frame-options", "sameorigin"));
        }
    }
}
