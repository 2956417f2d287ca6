/*
 * Holds one QPACK header table as a list of HeaderField entries. It is either the fixed 99-entry
 * static table, loaded by the constructor, or a dynamic table that starts empty and only grows
 * through Insert. Lookups return list positions: for the static table these are the standard
 * static indices, and for the dynamic table they are absolute insertion indices, because entries
 * are never removed. QpackCodec reads the counters directly, including ReceivedInsertCount when
 * unwrapping a Required Insert Count.
 */
namespace tordetor {
	internal sealed class QpackTable {
		/// <summary>
		/// Only the constructor consults this, to decide whether the static entries are loaded.
		/// </summary>
		private bool isDynamic;
		private BNu entries = new BNu();
		public long Counter = 0L;
		/// <summary>
		/// Incremented once per Insert and never decreased, so for a dynamic table it equals the
		/// entry count.
		/// </summary>
		private long insertCount = 0L;
		private long capacity = 0L;
		/// <summary>
		/// Running total of name length + value length + 32 per inserted entry.
		/// </summary>
		public long Size = 0L;
		/// <summary>
		/// Read by DecodeHeaders as the total insert count when it unwraps an encoded Required
		/// Insert Count.
		/// </summary>
		public long ReceivedInsertCount = 0L;

		public QpackTable(bool dynamic) {
			isDynamic = dynamic;
			if (!isDynamic) {
				LoadStaticTable();
			}
		}


		public long GetCapacity() {
			return capacity;
		}

		public void SetCapacity(long value) {
			capacity = value;
		}

		/// <summary>
		/// For a dynamic table this is also the absolute index the next Insert will use.
		/// </summary>
		public long GetInsertCount() {
			return insertCount;
		}


		/// <summary>
		/// Linear scan returning the lowest matching position, or -1. Names are compared with
		/// Lxj.BA, values exactly and case-sensitively. The value matters because static names
		/// repeat; for instance (":method", "GET") returns 17.
		/// </summary>
		public int FindEntry(string name, string value) {
			for (int index = 0; index < entries.Count; index++) {
				HeaderField field = (HeaderField)entries[index];
				if (Lxj.BA(field.GetName(), name) && field.GetValue().Equals(value)) {
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the first position with this name, so a repeated static name gives its earliest
		/// entry, such as 15 for :method.
		/// </summary>
		public int FindName(string name) {
			for (int index = 0; index < entries.Count; index++) {
				HeaderField field = (HeaderField)entries[index];
				if (Lxj.BA(field.GetName(), name)) {
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Callers must pass 0 to GetEntryCount() - 1; QpackCodec checks the range before calling.
		/// </summary>
		public HeaderField GetEntry(int index) {
			return (HeaderField)entries[index];
		}

		public int GetEntryCount() {
			return entries.Count;
		}

		public bool CanInsert(string name, string value) {
			return false;
		}

		/// <summary>
		/// Appends the entry, adds its cost to Size and bumps insertCount, then returns the new
		/// position. Example: a first insert of ("x-id", "abc") returns 0 and adds 4 + 3 + 32 = 39.
		/// </summary>
		public int Insert(string name, string value) {
			entries.Add(new HeaderField(name, value));
			Size += name.Length + value.Length + 32;
			insertCount++;
			return entries.Count - 1;
		}

		/// <summary>
		/// Each entry's position is its static index on the wire, so entries must not be reordered,
		/// added or removed. The list is replaced rather than appended to.
		/// </summary>
		private void LoadStaticTable() {
			entries = new BNu();
			entries.Add(new HeaderField(":authority", ""));
			entries.Add(new HeaderField(":path", "/"));
			entries.Add(new HeaderField("age", "0"));
			entries.Add(new HeaderField("content-disposition", ""));
			entries.Add(new HeaderField("content-length", "0"));
			entries.Add(new HeaderField("cookie", ""));
			entries.Add(new HeaderField("date", ""));
			entries.Add(new HeaderField("etag", ""));
			entries.Add(new HeaderField("if-modified-since", ""));
			entries.Add(new HeaderField("if-none-match", ""));
			entries.Add(new HeaderField("last-modified", ""));
			entries.Add(new HeaderField("link", ""));
			entries.Add(new HeaderField("location", ""));
			entries.Add(new HeaderField("referer", ""));
			entries.Add(new HeaderField("set-cookie", ""));
			entries.Add(new HeaderField(":method", "CONNECT"));
			entries.Add(new HeaderField(":method", "DELETE"));
			entries.Add(new HeaderField(":method", "GET"));
			entries.Add(new HeaderField(":method", "HEAD"));
			entries.Add(new HeaderField(":method", "OPTIONS"));
			entries.Add(new HeaderField(":method", "POST"));
			entries.Add(new HeaderField(":method", "PUT"));
			entries.Add(new HeaderField(":scheme", "http"));
			entries.Add(new HeaderField(":scheme", "https"));
			entries.Add(new HeaderField(":status", "103"));
			entries.Add(new HeaderField(":status", "200"));
			entries.Add(new HeaderField(":status", "304"));
			entries.Add(new HeaderField(":status", "404"));
			entries.Add(new HeaderField(":status", "503"));
			entries.Add(new HeaderField("accept", "*/*"));
			entries.Add(new HeaderField("accept", "application/dns-message"));
			entries.Add(new HeaderField("accept-encoding", "gzip, deflate, br"));
			entries.Add(new HeaderField("accept-ranges", "bytes"));
			entries.Add(new HeaderField("access-control-allow-headers", "cache-control"));
			entries.Add(new HeaderField("access-control-allow-headers", "content-type"));
			entries.Add(new HeaderField("access-control-allow-origin", "*"));
			entries.Add(new HeaderField("cache-control", "max-age=0"));
			entries.Add(new HeaderField("cache-control", "max-age=2592000"));
			entries.Add(new HeaderField("cache-control", "max-age=604800"));
			entries.Add(new HeaderField("cache-control", "no-cache"));
			entries.Add(new HeaderField("cache-control", "no-store"));
			entries.Add(new HeaderField("cache-control", "public, max-age=31536000"));
			entries.Add(new HeaderField("content-encoding", "br"));
			entries.Add(new HeaderField("content-encoding", "gzip"));
			entries.Add(new HeaderField("content-type", "application/dns-message"));
			entries.Add(new HeaderField("content-type", "application/javascript"));
			entries.Add(new HeaderField("content-type", "application/json"));
			entries.Add(new HeaderField("content-type", "application/x-www-form-urlencoded"));
			entries.Add(new HeaderField("content-type", "image/gif"));
			entries.Add(new HeaderField("content-type", "image/jpeg"));
			entries.Add(new HeaderField("content-type", "image/png"));
			entries.Add(new HeaderField("content-type", "text/css"));
			entries.Add(new HeaderField("content-type", "text/html; charset=utf-8"));
			entries.Add(new HeaderField("content-type", "text/plain"));
			entries.Add(new HeaderField("content-type", "text/plain;charset=utf-8"));
			entries.Add(new HeaderField("range", "bytes=0-"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains;preload"));
			entries.Add(new HeaderField("vary", "accept-encoding"));
			entries.Add(new HeaderField("vary", "origin"));
			entries.Add(new HeaderField("x-content-type-options", "nosniff"));
			entries.Add(new HeaderField("x-xss-protection", "1; mode=block"));
			entries.Add(new HeaderField(":status", "100"));
			entries.Add(new HeaderField(":status", "204"));
			entries.Add(new HeaderField(":status", "206"));
			entries.Add(new HeaderField(":status", "302"));
			entries.Add(new HeaderField(":status", "400"));
			entries.Add(new HeaderField(":status", "403"));
			entries.Add(new HeaderField(":status", "421"));
			entries.Add(new HeaderField(":status", "425"));
			entries.Add(new HeaderField(":status", "500"));
			entries.Add(new HeaderField("accept-language", ""));
			entries.Add(new HeaderField("access-control-allow-credentials", "FALSE"));
			entries.Add(new HeaderField("access-control-allow-credentials", "TRUE"));
			entries.Add(new HeaderField("access-control-allow-headers", "*"));
			entries.Add(new HeaderField("access-control-allow-methods", "get"));
			entries.Add(new HeaderField("access-control-allow-methods", "get, post, options"));
			entries.Add(new HeaderField("access-control-allow-methods", "options"));
			entries.Add(new HeaderField("access-control-expose-headers", "content-length"));
			entries.Add(new HeaderField("access-control-request-headers", "content-type"));
			entries.Add(new HeaderField("access-control-request-method", "get"));
			entries.Add(new HeaderField("access-control-request-method", "post"));
			entries.Add(new HeaderField("alt-svc", "clear"));
			entries.Add(new HeaderField("authorization", ""));
			entries.Add(new HeaderField("content-security-policy", "script-src 'none';object-src 'none';base-uri 'none'"));
			entries.Add(new HeaderField("early-data", "1"));
			entries.Add(new HeaderField("expect-ct", ""));
			entries.Add(new HeaderField("forwarded", ""));
			entries.Add(new HeaderField("if-range", ""));
			entries.Add(new HeaderField("origin", ""));
			entries.Add(new HeaderField("purpose", "prefetch"));
			entries.Add(new HeaderField("server", ""));
			entries.Add(new HeaderField("timing-allow-origin", "*"));
			entries.Add(new HeaderField("upgrade-insecure-requests", "1"));
			entries.Add(new HeaderField("user-agent", ""));
			entries.Add(new HeaderField("x-forwarded-for", ""));
			entries.Add(new HeaderField("x-frame-options", "deny"));
			entries.Add(new HeaderField("x-frame-options", "sameorigin"));
		}
	}
}
