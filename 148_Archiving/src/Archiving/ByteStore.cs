/*
 * Maps strings to byte arrays in a Hashtable; adding an existing key throws ArgumentException, and
 * Get returns null for a missing key.
 */
using System.Collections;

namespace Archiving {
	internal sealed class ByteStore {
		private Hashtable table;

		public ByteStore() {
			table = new Hashtable();
		}

		public void Add(string str, byte[] hash) {
			table.Add(str, hash);
		}

		public byte[] Get(string str) {
			if (table.ContainsKey(str)) {
				return (byte[]) table[str];
			}
			return null;
		}
	}
}
