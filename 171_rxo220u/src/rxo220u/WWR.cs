/*
 * Parses one setting line into a key, an optional bracketed index and a value, split at the first
 * '='. A line with no '=' is key-only. A value that begins with a double quote loses its quotes
 * and, on request, has its backslash escapes resolved. O and w convert the value on demand and
 * throw WWf with code 202 when it does not fit, and n turns the index text into an int lazily.
 */
using System;



using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// A setting parsed from text of the form key[index]=value.
	/// </summary>
	internal class WWR {
		public WWR(string text) : this(text, false) {
		}
		private string key = "";
		private string value = "";
		private bool keyOnly = false;
		private int index = - 1;
		private string indexText = "";
		public WWR(string text, bool unescape) {
			// Null or empty text leaves the key and value empty, keyOnly false and the index at
			// -1.
			if (text == null || text.Length == 0)
				return ;
			int pos = text.IndexOf("=");
			if (pos == - 1) {
				keyOnly = true;
				key = text.Trim();
			} else {
				key = cuZ.m(text, 0, pos).Trim();
				if (pos < text.Length - 1)
					this.value = cuZ.l(text, pos + 1).Trim();
				// Only a leading quote starts unquoting; the closing quote is dropped only when it
				// is the last character.
				if (this.value.StartsWith("\"")) {
					int end = this.value.Length;
					if (this.value[end - 1] == '\"')
						end--;
					this.value = cuZ.m(this.value, 1, end);
					if (unescape) {
						ckS builder = new ckS();
						int i = 0;
						while (i < this.value.Length) {
							// \r, \n and \t become control characters, and any other escaped
							// character is kept without its backslash, so "\q" gives "q". A
							// backslash in last place stays as it is.
							if (this.value[i] == '\\' && i + 1 < this.value.Length) {
								i++;
								if (this.value[i] == 'r')
									builder.Mg('\r');
								else if (this.value[i] == 'n')
									builder.Mg('\n');
								else if (this.value[i] == 't')
									builder.Mg('\t');
								else
									builder.Mg(this.value[i]);
							} else
								builder.Mg(this.value[i]);
							i++;
						}
						this.value = builder.ToString();
					}
				}
			}
			// The bracketed part is cut out of the key into indexText; if there is no ']', the
			// rest of the key is taken.
			pos = key.IndexOf("[");
			if (pos != - 1) {
				int end = key.IndexOf("]", pos);
				if (end < 0)
					end = key.Length;
				if (end != pos)
					indexText = cuZ.m(key, pos + 1, end).Trim();
				key = cuZ.m(key, 0, pos) + (end == key.Length?"":cuZ.l(key, end + 1));
			}
		}
		public int n() {
			// A failed parse leaves -1, which is also the value that triggers another attempt on
			// the next call.
			if (index < 0) {
				try {
					index = int.Parse(indexText);
				} catch (Exception) {
				}
			}
			return index;
		}
		public bool m() {
			return keyOnly;
		}
		public bool f(string name) {
			return pO.QN(key, name);
		}
		public string q() {
			return value;
		}
		public string x() {
			return value;
		}
		public bool O() {
			string normalized = value.ToLower().Trim();
			// The comparison ignores case and surrounding spaces: " Yes " gives true, while "2"
			// throws.
			if (normalized.Equals("1") || normalized.Equals("yes") || normalized.Equals("true"))
				return true;
			if (normalized.Equals("0") || normalized.Equals("no") || normalized.Equals("false"))
				return false;
			throw new WWf(202, "Error parsing boolean value \"" + key + "\": [" + value + "]");
		}
		public int w() {
			string normalized = value.ToLower().Trim();
			try {
				// Because the value was already lowercased, "0X1F" also takes the hex path through
				// pO.YD with the prefix removed.
				if (normalized.StartsWith("0x"))
					return (int) pO.YD(cuZ.l(normalized, 2));
				return int.Parse(normalized);
			} catch (Exception) {
				throw new WWf(202, "Error parsing integer value \"" + key + "\": [" + value + "]");
			}
		}
	}
}
