namespace QueryEngine {

	/// <summary>
	/// Decomposes a URI into a tree-like structure.
	/// <code>
	/// Example:
	///   <br/> URI = "start;xxx=yyy; zzz=(a=32, b, c=2)"
	///   <br/> Parameter zzz = c=2, a=32, b
	/// </code>
	/// </summary>
	internal	sealed class ParameterParser {
		/// <summary>
		/// URI
		/// </summary>
		private	string text;

		/// <summary>
		/// Parameter names
		/// </summary>
		private	TypedList<string> names;

		/// <summary>
		/// Parameters by name
		/// </summary>
		private	SynchronizedTable<string, ParameterNode> parameters;

		/// <summary>
		/// Decomposes a URI
		/// </summary>
		/// <param name="s">URI</param>
		public	void Parse(string s) {
			// Each call starts from empty state. names keeps every name in the order read, while
			// the table keeps only the last value given for a name.
			this.text = s;
			this.names = new TypedList<string>();
			this.parameters = new SynchronizedTable<string, ParameterNode>();
			Tokenizer tok = new Tokenizer(s);
			string id;
			
			// Each top-level entry must be name = value. An empty name or a missing value stops
			// parsing without error, but a missing "=" throws through Expect.
			while((id = tok.NextToken()) != null && id.Length > 0) {
				this.Expect(tok, "=");
				object val = ReadValue(tok);
				if(id != null && id.Length > 0 && val != null) {
					// Names are stored in upper case, so Find matches only upper-case names.
					ParameterNode fd = new ParameterNode(id.ToUpper(), val);
					this.names.Add(fd.GetName());
					// Swap replaces an earlier entry with the same name, so the last duplicate
					// wins, though names lists it twice.
					this.parameters.Swap(fd.GetName(), fd);
				}
				else break;
			}
		}

		/// <summary>
		/// Returns an URI parameter or <c>null</c> if no such parameter exists.
		/// </summary>
		/// <param name="s">Parameter name</param>
		/// <returns>Parameter or <c>null</c></returns>
		public	ParameterNode Find(string s) {
			ParameterNode ret = this.parameters.GetItem(s);
			return ret;
		}

		/// <summary>
		/// Creates a list structure for a set of parameters
		/// </summary>
		/// <param name="tok">Tokenizer</param>
		/// <returns>Structure</returns>
		private	CellBatch ReadList(Tokenizer tok) {
			CellBatch ret = new CellBatch();
			while(true) {
				// A list is one or more "(name=value)" groups written back to back. The loop stops
				// at the first following token that is not "(".
				this.Expect(tok, "(");
				string id = tok.NextToken();
				this.Expect(tok, "=");
				object val = ReadValue(tok);
				this.Expect(tok, ")");
				ParameterNode fd = new ParameterNode(id.ToUpper(), val);
				ret.Add(fd);
				string nt = tok.PeekToken();
				if(nt == null || nt.Equals("(") == false) break;
			}
			CellBatch r;
			r = ret;
			return r;
		}

		/// <summary>
		/// Reads a value
		/// </summary>
		/// <param name="tok">Tokenizer</param>
		/// <returns>Value or <c>null</c></returns>
		private	object ReadValue(Tokenizer tok) {
			// The token is only peeked here so that a quote or "(" can choose the branch before
			// anything is consumed.
			string nt = tok.PeekToken();
			object ret;
			if(StringUtil.IsNullOrEmpty(nt)) ret = null;
			else if(nt.Equals("\"")) {
				TextBuilder sb = new TextBuilder();
				tok.NextToken();
				// Tokens between quotes are joined with nothing between them, because the
				// tokenizer drops whitespace. For example "a b" yields "ab".
				while(true) {
					nt = tok.PeekToken();
					// Input that ends inside a quoted value fails through Expect with a position.
					if(StringUtil.IsNullOrEmpty(nt)) this.Expect(tok, "\"");
					if(nt.Equals("\"")) {
						tok.NextToken();
						ret = sb.ToString();
						break;
					}
					else {
						tok.NextToken();
						sb.Append(nt);
					}
				}
			}
			else if(nt.Equals("(")) {
				CellBatch arr = this.ReadList(tok);
				ret = arr;
			}
			else ret = tok.NextToken();
			return ret;
		}

		/// <summary>
		/// Checks the next element on the tokenizer.
		/// </summary>
		/// <param name="tok">Tokenizer</param>
		/// <param name="s">Token expected</param>
		private	void Expect(Tokenizer tok, string s) {
			string nt = tok.NextToken();
			if(nt != null && nt.Equals(s)) return;
			string message = "Expected {0} but found {1} instead at position {2}.";
			string[] paras = new string[3];
			paras[0] = s;
			paras[1] = nt;
			paras[2] = string.Concat(tok.GetPosition());
			this.Fail(StringUtil.FormatMessage(message, paras));
		}

		/// <summary>
		/// Throws an exception
		/// </summary>
		/// <param name="s">Message</param>
		private	void Fail(string s) {
			throw new System.Exception("Malformed Oracle Parameters: " + this.text + "\r\n " + s);
		}
		
		/// <summary>
		/// This class implements a tokenizer
		/// </summary>
		internal	sealed class Tokenizer {
			/// <summary>
			/// URI
			/// </summary>
			private	string text;

			/// <summary>
			/// Position
			/// </summary>
			private	int position;

			/// <summary>
			/// Current identifier
			/// </summary>
			private	TextBuilder builder;

			/// <summary>
			/// Creates a new instance of the <see cref="Tokenizer"/> class.
			/// </summary>
			/// <param name="param">URI</param>
			public	Tokenizer(string param) {
				this.text = param;
				this.position = 0;
				this.builder = new TextBuilder();
			}

			/// <summary>
			/// Returns the next identifier without modifying the position
			/// </summary>
			/// <returns>Identifier or <c>null</c></returns>
			public	string PeekToken() {
				// Only the position has to be restored, because NextToken always clears the
				// builder before it returns.
				int tmp = this.position;
				string ret = this.NextToken();
				this.position = tmp;
				return ret;
			}

			/// <summary>
			/// Returns the next identifier
			/// </summary>
			/// <returns>Identifier or <c>null</c></returns>
			public	string NextToken() {
				// Returns null only at the very end of the input. Trailing whitespace gives an
				// empty string instead, which Parse and ReadValue treat as end.
				if(this.position >= this.text.Length) return null;
				char ch;
				while(this.position < this.text.Length) {
					ch = this.text[this.position];
					if(ch != ' ' && ch != '\r' && ch != '\n' && ch != '\t') {
						// A delimiter ends a pending word without being consumed. If no word is
						// pending, the delimiter becomes a one-character token. For example "a=(b"
						// gives "a", "=", "(", "b".
						if(ch == '=' || ch == '(' || ch == ')' || ch == '"') {
							if(this.builder.GetLength() == 0) {
								this.builder.Append(ch);
								this.position++;
							}
							break;
						}
						else {
							this.builder.Append(ch);
							this.position++;
						}
					}
					else {
						// Whitespace ends a pending word; otherwise it is skipped.
						if(this.builder.GetLength() > 0) break;
						this.position++;
					}
				}
				string d = this.builder.ToString();
				this.builder.SetLength(0);
				return d;
			}

			/// <summary>
			/// Position
			/// </summary>
			/// <returns>Position</returns>
			public	int GetPosition() {
				int ret = this.position;
				return ret;
			}
		}
	}
}
