/*
 * Keeps an HPACK-style header table in one list. A blank placeholder sits at position 0, the 61
 * fixed static entries at 1 to 61, and dynamic entries from 62 onward, newest first. Add inserts
 * at 62 and grows a running size; Evict drops entries from the tail, where the oldest one sits,
 * until that size fits a limit. IndexOf and IndexOfName search everything after the placeholder.
 * The constructor runs Reset, and Reset also empties the dynamic part.
 */
namespace tordetor {

	internal sealed class HpackTable {
		/// <summary>
		/// Positions in this list are the wire indices, so nothing may be inserted before position
		/// 62.
		/// </summary>
		private BNu entries = new BNu();
		/// <summary>
		/// Sum of name length + value length + 32 over the dynamic entries only; static entries
		/// never count.
		/// </summary>
		private int size = 0;

		internal HpackTable() {
			Reset();
		}

		/// <summary>
		/// Rebuilds the list from scratch and zeroes size, discarding every dynamic entry. The
		/// blank first entry keeps the real entries at their 1-based indices.
		/// </summary>
		public void Reset() {
			size = 0;
			entries.Clear();
			entries.Add(new HeaderField("", ""));
			entries.Add(new HeaderField(":authority", ""));
			entries.Add(new HeaderField(":method", "GET"));
			entries.Add(new HeaderField(":method", "POST"));
			entries.Add(new HeaderField(":path", "/"));
			entries.Add(new HeaderField(":path", "/index.html"));
			entries.Add(new HeaderField(":scheme", "http"));
			entries.Add(new HeaderField(":scheme", "https"));
			entries.Add(new HeaderField(":status", "200"));
			entries.Add(new HeaderField(":status", "204"));
			entries.Add(new HeaderField(":status", "206"));
			entries.Add(new HeaderField(":status", "304"));
			entries.Add(new HeaderField(":status", "400"));
			entries.Add(new HeaderField(":status", "404"));
			entries.Add(new HeaderField(":status", "500"));
			entries.Add(new HeaderField("accept-charset", ""));
			entries.Add(new HeaderField("accept-encoding", "gzip, deflate"));
			entries.Add(new HeaderField("accept-language", ""));
			entries.Add(new HeaderField("accept-ranges", ""));
			entries.Add(new HeaderField("accept", ""));
			entries.Add(new HeaderField("access-control-allow-origin", ""));
			entries.Add(new HeaderField("age", ""));
			entries.Add(new HeaderField("allow", ""));
			entries.Add(new HeaderField("authorization", ""));
			entries.Add(new HeaderField("cache-control", ""));
			entries.Add(new HeaderField("content-disposition", ""));
			entries.Add(new HeaderField("content-encoding", ""));
			entries.Add(new HeaderField("content-language", ""));
			entries.Add(new HeaderField("content-length", ""));
			entries.Add(new HeaderField("content-location", ""));
			entries.Add(new HeaderField("content-range", ""));
			entries.Add(new HeaderField("content-type", ""));
			entries.Add(new HeaderField("cookie", ""));
			entries.Add(new HeaderField("date", ""));
			entries.Add(new HeaderField("etag", ""));
			entries.Add(new HeaderField("expect", ""));
			entries.Add(new HeaderField("expires", ""));
			entries.Add(new HeaderField("from", ""));
			entries.Add(new HeaderField("host", ""));
			entries.Add(new HeaderField("if-match", ""));
			entries.Add(new HeaderField("if-modified-since", ""));
			entries.Add(new HeaderField("if-none-match", ""));
			entries.Add(new HeaderField("if-range", ""));
			entries.Add(new HeaderField("if-unmodified-since", ""));
			entries.Add(new HeaderField("last-modified", ""));
			entries.Add(new HeaderField("link", ""));
			entries.Add(new HeaderField("location", ""));
			entries.Add(new HeaderField("max-forwards", ""));
			entries.Add(new HeaderField("proxy-authenticate", ""));
			entries.Add(new HeaderField("proxy-authorization", ""));
			entries.Add(new HeaderField("range", ""));
			entries.Add(new HeaderField("referer", ""));
			entries.Add(new HeaderField("refresh", ""));
			entries.Add(new HeaderField("retry-after", ""));
			entries.Add(new HeaderField("server", ""));
			entries.Add(new HeaderField("set-cookie", ""));
			entries.Add(new HeaderField("strict-transport-security", ""));
			entries.Add(new HeaderField("transfer-encoding", ""));
			entries.Add(new HeaderField("user-agent", ""));
			entries.Add(new HeaderField("vary", ""));
			entries.Add(new HeaderField("via", ""));
			entries.Add(new HeaderField("www-authenticate", ""));
		}

		public HeaderField GetEntry(int index) {
			return (HeaderField)entries[index];
		}

		/// <summary>
		/// Removes from the end and subtracts the same cost Add charged. Example: size 100, maxSize
		/// 60, oldest entry costs 45; one removal leaves 55 and the loop stops.
		/// </summary>
		public void Evict(int maxSize) {
			while (size > maxSize) {
				int last = entries.Count - 1;
				HeaderField field = (HeaderField)entries[last];
				entries.Remove(field);
				size -= field.GetName().Length + field.GetValue().Length + 32;
			}
		}

		/// <summary>
		/// Add never evicts, so callers use Evict to keep size within a limit. Inserting at 62
		/// pushes older dynamic entries one index later. Example: ("x-a", "1") adds 3 + 1 + 32 = 36
		/// to size, and a later Add moves it to 63.
		/// </summary>
		public void Add(string name, string value) {
			entries.Insert(62, new HeaderField(name, value));
			size += name.Length + value.Length + 32;
		}

		/// <summary>
		/// Exact, case-sensitive match on both name and value. The scan starts at 1 to skip the
		/// placeholder, so a static entry wins when one matches; -1 means no match.
		/// </summary>
		public int IndexOf(HeaderField field) {
			for (int index = 1; index < entries.Count; index++) {
				HeaderField entry = (HeaderField)entries[index];
				if (entry.GetName().Equals(field.GetName()) && entry.GetValue().Equals(field.GetValue())) {
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Same scan by name only; it returns the lowest index, so a static name is found before a
		/// dynamic one.
		/// </summary>
		public int IndexOfName(string name) {
			for (int index = 1; index < entries.Count; index++) {
				if (((HeaderField)entries[index]).GetName().Equals(name)) {
					return index;
				}
			}

			return -1;
		}
	}
}
