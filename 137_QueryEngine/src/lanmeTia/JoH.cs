using System;

namespace lanmeTia {
	/// <summary>
	/// This class encapsulates a key/value pair included in an HTTP header, in the
	/// form "key=value". A quoted value has its quotes removed. Text enclosed in
	/// square brackets in the key, such as:
	/// 
	/// "name [200]"
	/// 
	/// is removed from the key and kept as a separate token.
	/// </summary>
	internal sealed class JoH {


        private string key = "";


        private string value = "";


        private bool keyOnly = false;


        private int number = -1;


        private string token = "";


		/// <summary>
		/// Encode a key/value pair for the purpose of inserting this string as an
		/// HTTP header.
		/// </summary>
		public JoH(string text) : this(text, false) {
		}


		/// <summary>
		/// Encode a key/value pair for the purpose of inserting this string as an
		/// HTTP header. When unescape is true, the escape sequences \r, \n and \t
		/// and other backslash escapes in a quoted value are resolved.
		/// </summary>
		public JoH(string text, bool unescape) {
			// Null or empty text leaves every field at its default: empty key, value and token,
			// and keyOnly false.
			bool empty = text == null || text.Length == 0;
			if (empty) {
			} else {
				// Only the first '=' splits, so "a=b=c" gives key "a" and value "b=c".
				int pos = text.IndexOf("=", StringComparison.Ordinal);
				bool e = pos == -1;
				if (e) {
					this.keyOnly = true;
					this.key = text.Trim();
				} else {
					this.key = Job.S(text, 0, pos).Trim();
					// A trailing '=' such as "a=" leaves the value empty, but keyOnly stays false.
					e = pos < (text.Length - 1);
					if (e) {
						this.value = Job.oQ(text, pos + 1).Trim();
					}
					// The opening quote is always dropped, but the closing one only when present.
					// An unterminated quoted value keeps all its text after the opening quote.
					e = this.value.StartsWith("\"", StringComparison.Ordinal);
					if (e) {
						int end = this.value.Length;
						e = this.value[end - 1] == '"';
						if (e) {
							end--;
						}
						this.value = Job.S(this.value, 1, end);
						e = unescape;
						if (e) {
							Jqb builder = new Jqb();
							for (int i = 0; i < this.value.Length; i++) {
								// A backslash as the last character is kept as is. Any escape
								// other than r, n or t yields the escaped character, so a
								// backslash before a quote gives just the quote.
								bool escaped = this.value[i] == '\\' && (i + 1) < this.value.Length;
								if (escaped) {
									i++;
									e = this.value[i] == 'r';
									if (e) {
										builder.VF('\r');
									} else {
										e = this.value[i] == 'n';
										if (e) {
											builder.VF('\n');
										} else {
											e = this.value[i] == 't';
											if (e) {
												builder.VF('\t');
											} else {
												builder.VF(this.value[i]);
											}
										}
									}
								} else {
									builder.VF(this.value[i]);
								}
							}
							this.value = builder.C();
						}
					}
				}
				// Only the first '[' is used. Without a closing ']' the token runs to the end of
				// the key.
				pos = this.key.IndexOf("[", StringComparison.Ordinal);
				e = pos != -1;
				if (e) {
					int end = this.key.IndexOf("]", pos, StringComparison.Ordinal);
					e = end < 0;
					if (e) {
						end = this.key.Length;
					}
					e = end != pos;
					if (e) {
						this.token = Job.S(this.key, pos + 1, end).Trim();
					}
					// Text after ']' is kept, but the key is not trimmed again. "name [200]" gives
					// key "name " and token "200".
					this.key = Job.S(this.key, 0, pos) + ((end == this.key.Length) ? "" : Job.oQ(this.key, end + 1));
				}
			}
		}



		/// <summary>
		/// Retrieve the bracketed token as an integer, or -1 if it is not a number.
		/// </summary>
		public int q() {
			// Only non-negative results are cached. A failed parse keeps -1 and is retried on
			// every call, and a negative token is parsed again each time.
			bool parsed = this.number >= 0;
			if (!parsed) {
				try {
					this.number = int.Parse(this.token);
				} catch (Exception) {
				}
			}
			return this.number;
		}

		/// <summary>
		/// Retrieve the text that was enclosed in square brackets in the key.
		/// </summary>
		public string S() {
			return this.token;
		}

		/// <summary>
		/// Returns true if the header consists of a key only, without "=".
		/// </summary>
		public bool C() {
			return this.keyOnly;
		}

		/// <summary>
		/// Returns true if this header contains the token provided.
		/// </summary>
		/// <param name="name">
		/// Token is any value that might be stored in the key name of a header. For
		/// instance, the cookie has key names of "path" and "domain", so passing
		/// those values would return true.
		/// </param>
		public bool G(string name) {
			return Job.ov(this.key, name);
		}

		/// <summary>
		/// Retrieves the key name.
		/// </summary>
		public string l() {
			return this.key;
		}

		/// <summary>
		/// Retrieves the "value" in a key=value pair when there is such a value.
		/// </summary>
		public string D() {
			return this.value;
		}

		/// <summary>
		/// Retrieves the "value" in a key=value pair when there is such a value.
		/// </summary>
		public string U() {
			return this.value;
		}

		/// <summary>
		/// Interprets the value as a boolean and returns the result. A true value is
		/// one of "1", "yes", or "true". False is "0", "no", or "false". The test is
		/// case insensitive.
		/// </summary>
		public bool p() {
			// Lowercasing uses the invariant culture, so the word comparisons do not depend on the
			// system locale. Anything unrecognised throws Ze with code 202, naming the key and the
			// raw value.
			string a = this.value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
			bool d;
			bool b = a.Equals("1") || a.Equals("yes") || a.Equals("true");
			if (b) {
				d = true;
			} else {
				b = a.Equals("0") || a.Equals("no") || a.Equals("false");
				if (b) {
					d = false;
				} else {
					int e = 202;
					string[] c = new string[5];
					c[0] = "Error parsing boolean value \"";
					c[1] = this.key;
					c[2] = "\": [";
					c[3] = this.value;
					c[4] = "]";
					throw new Ze(e, string.Concat(c));
				}
			}
			return d;
		}

		/// <summary>
		/// Interprets the value as an integer and returns the result. The values
		/// "1", "yes" and "true" give 1, "0", "no" and "false" give 0. If the value
		/// starts with 0x, then the value is interpreted as a base-16 number.
		/// Otherwise, the value is interpreted as a base-10 number.
		/// </summary>
		public int t() {
			string a = this.value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
			int c;
			bool d = a.Equals("1") || a.Equals("yes") || a.Equals("true");
			if (d) {
				c = 1;
			} else {
				d = a.Equals("0") || a.Equals("no") || a.Equals("false");
				if (d) {
					c = 0;
				} else {
					try {
						// The prefix is tested after lowercasing, so 0X is accepted too.
						d = a.StartsWith("0x", StringComparison.Ordinal);
						if (d) {
							c = (int)Job.oT(Job.oQ(a, 2));
						} else {
							c = int.Parse(a);
						}
					} catch (Exception) {
						int e = 202;
						string[] f = new string[5];
						f[0] = "Error parsing integer value \"";
						f[1] = this.key;
						f[2] = "\": [";
						f[3] = this.value;
						f[4] = "]";
						throw new Ze(e, string.Concat(f));
					}
				}
			}
			return c;
		}

		/// <summary>
		/// Interprets the value as a long and returns the result. If the value
		/// starts with 0x, then the value is interpreted as a base-16 number.
		/// Otherwise, the value is interpreted as a base-10 number.
		/// </summary>
		public long I() {
			// Unlike t, the words yes, no, true and false are not accepted here.
			string a = this.value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
			long c;
			try {
				bool d = a.StartsWith("0x", StringComparison.Ordinal);
				if (d) {
					c = Job.oW(Job.oQ(a, 2));
				} else {
					c = long.Parse(a);
				}
			} catch (Exception) {
				int e = 202;
				string[] f = new string[5];
				f[0] = "Error parsing long value \"";
				f[1] = this.key;
				f[2] = "\": [";
				f[3] = this.value;
				f[4] = "]";
				throw new Ze(e, string.Concat(f));
			}
			return c;
		}
	}
}
